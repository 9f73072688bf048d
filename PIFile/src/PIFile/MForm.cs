/*
 * The main window of the program. Main sets up exception logging, lets only one instance run, and
 * runs MForm. MForm loads Configs, restores the saved window bounds and installs itself as a
 * message filter. When the window is shown it opens the data file through DataStore, whose
 * CheckPassword, LoadCategory and LoadItem events ask for the password and build the tree,
 * attaching items to the category loaded last. Selecting a node decrypts it into the view, and
 * later edits encrypt the view back into its DataItem; bShowing keeps filling from counting as
 * editing. Input restarts a lock timer, and closing saves the file and the configuration.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.Cryptography;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTree;

#endregion

namespace PIFile
{
	/// <summary>
	/// Carries a password to check and the file version; a handler sets CheckPassed to accept it.
	/// </summary>
	internal class CheckPasswordEventArgs : EventArgs
	{
		public bool CheckPassed;

		public int Version;

		public byte[] Password;

		/// <summary>
		/// The password text set by a handler; Store_CheckPassword leaves null here when the user
		/// cancels.
		/// </summary>
		public string Pwd;

		/// <summary>
		/// DefAction is not stored, and Pwd is left unset here.
		/// </summary>
		public CheckPasswordEventArgs(bool DefAction, byte[] Pwd, int iVer) : base()
		{
			// Starts false, so a handler that leaves it alone rejects the password.
			CheckPassed = false;
			Version = iVer;
			Password = Pwd;
		}
	}

	/// <summary>
	/// A handler fills Password with the text the user entered.
	/// </summary>
	internal class PromptPasswordEventArgs : EventArgs
	{
		public string Password;

		public PromptPasswordEventArgs() : base()
		{

		}
	}

	/// <summary>
	/// Name and icon of one category as DataStore loads it; Store_LoadCategory turns them into a
	/// root node.
	/// </summary>
	internal class CategoryEventArgs : EventArgs
	{
		public int IconIndex;

		public string Name;

		public CategoryEventArgs() : base()
		{

		}
	}

	/// <summary>
	/// One loaded record whose Description is still encrypted; Store_LoadItem decrypts it for the
	/// node text.
	/// </summary>
	internal class ItemEventArgs : EventArgs
	{

		public DataItem AItem;

		public ItemEventArgs() : base()
		{

		}
	}

	/// <summary>
	/// The main window: the categories and items of the data file as a tree, and the selected one
	/// shown decrypted for editing. Edits are written back encrypted as they are typed.
	/// </summary>
	internal class MForm : System.Windows.Forms.Form, IMessageFilter
	{
		private System.Windows.Forms.MenuStrip MainMenu;
		private System.Windows.Forms.ToolStripMenuItem EditMenu;
		private System.Windows.Forms.ToolStripMenuItem SaveItem;
		private System.Windows.Forms.ToolStripMenuItem ImportItem;
		private System.Windows.Forms.ToolStripMenuItem ExportItem;
		private System.Windows.Forms.ToolStripMenuItem FieldNamesItem;
		private Infragistics.Win.UltraWinTree.UltraTree Tree;
		private System.Windows.Forms.ImageList Images;
		private System.Windows.Forms.Panel ViewPanel;
		private System.Windows.Forms.Panel ItemPanel;
		private System.Windows.Forms.TextBox DescBox;
		private System.Windows.Forms.NumericUpDown IconBox;
		private System.Windows.Forms.ComboBox TypeBox;
		/// <summary>
		/// ShowView and StoreView map boxes 0 to 6 onto Info1 to Info7 of the shown DataItem.
		/// </summary>
		private System.Windows.Forms.Label[] InfoLabels;
		private System.Windows.Forms.TextBox[] InfoBoxes;
		private System.Windows.Forms.TextBox NoteBox;
		private Infragistics.Win.UltraWinStatusBar.UltraStatusBar StatusBar;
		private System.Windows.Forms.Timer LockTimer;
		private System.ComponentModel.IContainer components;

		// Default field label keys in MsgStrings, by type, as FieldNameForm reads them.
		private static string[] LabelKeys = new string[] { "Gen", "Credit", "Per", "Login", "Acct" };

		private Configs Conf;
		private DataStore Store;
		private AppRes Res;
		/// <summary>
		/// The category node added most recently during a load; Store_LoadItem puts items under it,
		/// so items attach to whichever category came before them.
		/// </summary>
		private UltraTreeNode LastCat;
		/// <summary>
		/// The node the view shows and StoreView writes to; it is kept through a lock so the view
		/// can be shown again.
		/// </summary>
		private UltraTreeNode CurNode;
		/// <summary>
		/// True while controls are being filled, so View_Changed does not write a half-filled view
		/// back into the node.
		/// </summary>
		private bool bShowing;

		public MForm()
		{
			Res = new AppRes();
			Conf = new Configs();
			Conf.Load();

			InitializeComponent();

			// Configs.Load leaves WinBound at zero size when nothing was saved, so a first start
			// keeps the default position and the 660 by 480 client size.
			if (Conf.WinBound.Width > 0 && Conf.WinBound.Height > 0)
			{
				this.StartPosition = FormStartPosition.Manual;
				// Bounds are applied after InitializeComponent, so its ClientSize does not
				// overwrite them.
				this.Bounds = Conf.WinBound;
			}
			// The filter lets PreFilterMessage see input for the timed lock; MForm_FormClosing
			// removes it.
			Application.AddMessageFilter(this);
		}

		[STAThread]
		public static void Main()
		{
			AppExcept AE = new AppExcept("PIFile.log");
			Application.ThreadException += new ThreadExceptionEventHandler(AE.OnThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AE.OnUnhandledException);

			AppSingleInst Inst = new AppSingleInst("PIFile");
			if (Inst.IsRunning())
			{
				// A second launch only brings the running window forward and exits without opening
				// any file.
				IntPtr hWnd = Inst.GetRunningWindow(Process.GetCurrentProcess().ProcessName);
				// Only Windows lets one program bring another's window forward.
				if (hWnd != IntPtr.Zero && Environment.OSVersion.Platform == PlatformID.Win32NT)
					SetForegroundWindow(hWnd);
				Inst.Close();
				return;
			}

			try
			{
				Application.EnableVisualStyles();
				Application.Run(new MForm());
			}
			finally
			{
				// In a finally block, so the instance is released and closed even when the form
				// throws.
				Inst.Release();
				Inst.Close();
			}
		}

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.MainMenu = new System.Windows.Forms.MenuStrip();
			this.Tree = new Infragistics.Win.UltraWinTree.UltraTree();
			this.Images = new System.Windows.Forms.ImageList(this.components);
			this.ViewPanel = new System.Windows.Forms.Panel();
			this.ItemPanel = new System.Windows.Forms.Panel();
			this.DescBox = new System.Windows.Forms.TextBox();
			this.IconBox = new System.Windows.Forms.NumericUpDown();
			this.TypeBox = new System.Windows.Forms.ComboBox();
			this.NoteBox = new System.Windows.Forms.TextBox();
			this.StatusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			this.LockTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Tree)).BeginInit();
			this.SuspendLayout();
			// 
			// MainMenu
			// 
			ToolStripMenuItem FileMenu = new ToolStripMenuItem("&File");
			FileMenu.DropDownItems.Add(NewMenuItem("NewFileItem", "&New...", Keys.None, new EventHandler(this.NewFileItem_Click)));
			FileMenu.DropDownItems.Add(NewMenuItem("OpenItem", "&Open...", Keys.Control | Keys.O, new EventHandler(this.OpenItem_Click)));
			this.SaveItem = NewMenuItem("SaveItem", "&Save", Keys.Control | Keys.S, new EventHandler(this.SaveItem_Click));
			this.ImportItem = NewMenuItem("ImportItem", "&Import from XML...", Keys.None, new EventHandler(this.ImportItem_Click));
			this.ExportItem = NewMenuItem("ExportItem", "&Export to XML...", Keys.None, new EventHandler(this.ExportItem_Click));
			FileMenu.DropDownItems.AddRange(new ToolStripItem[] { this.SaveItem, new ToolStripSeparator(), this.ImportItem, this.ExportItem, new ToolStripSeparator() });
			FileMenu.DropDownItems.Add(NewMenuItem("ExitItem", "E&xit", Keys.None, new EventHandler(this.ExitItem_Click)));
			this.EditMenu = new ToolStripMenuItem("&Edit");
			this.EditMenu.DropDownItems.Add(NewMenuItem("NewCatItem", "New &Category", Keys.None, new EventHandler(this.NewCatItem_Click)));
			this.EditMenu.DropDownItems.Add(NewMenuItem("NewInfoItem", "New &Item", Keys.Control | Keys.N, new EventHandler(this.NewInfoItem_Click)));
			this.EditMenu.DropDownItems.Add(NewMenuItem("DeleteItem", "&Delete", Keys.None, new EventHandler(this.DeleteItem_Click)));
			this.EditMenu.DropDownItems.Add(NewMenuItem("FindItem", "&Find...", Keys.Control | Keys.F, new EventHandler(this.FindItem_Click)));
			ToolStripMenuItem ToolsMenu = new ToolStripMenuItem("&Tools");
			ToolsMenu.DropDownItems.Add(NewMenuItem("OptionsItem", "&Options...", Keys.None, new EventHandler(this.OptionsItem_Click)));
			this.FieldNamesItem = NewMenuItem("FieldNamesItem", "Field &Names...", Keys.None, new EventHandler(this.FieldNamesItem_Click));
			ToolsMenu.DropDownItems.Add(this.FieldNamesItem);
			this.MainMenu.Items.AddRange(new ToolStripItem[] { FileMenu, this.EditMenu, ToolsMenu });
			this.MainMenu.Name = "MainMenu";
			// 
			// Images: placeholders for the icon art, which is missing.
			// 
			for (int i = 0; i < 8; i++)
				this.Images.Images.Add(new Bitmap(16, 16));
			// 
			// Tree
			// 
			this.Tree.Dock = System.Windows.Forms.DockStyle.Left;
			this.Tree.HideSelection = false;
			this.Tree.ImageList = this.Images;
			this.Tree.Name = "Tree";
			this.Tree.Width = 220;
			this.Tree.TabIndex = 0;
			this.Tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Tree_AfterSelect);
			// 
			// ViewPanel: name and icon of a category or item; ItemPanel: the rest of an item.
			// 
			this.ViewPanel.AutoScroll = true;
			this.ViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ViewPanel.Name = "ViewPanel";
			this.ViewPanel.TabIndex = 1;
			this.ViewPanel.Visible = false;
			AddRow(this.ViewPanel, 0, "&Description:", this.DescBox);
			this.DescBox.MaxLength = DataItem.DescCharLen;
			this.DescBox.Name = "DescBox";
			this.DescBox.TextChanged += new System.EventHandler(this.View_Changed);
			AddRow(this.ViewPanel, 1, "&Icon:", this.IconBox);
			this.IconBox.Maximum = this.Images.Images.Count - 1;
			this.IconBox.Name = "IconBox";
			this.IconBox.Width = 60;
			this.IconBox.ValueChanged += new System.EventHandler(this.View_Changed);
			this.ItemPanel.Location = new System.Drawing.Point(0, 54);
			this.ItemPanel.Name = "ItemPanel";
			this.ItemPanel.Size = new System.Drawing.Size(420, 380);
			this.ViewPanel.Controls.Add(this.ItemPanel);
			AddRow(this.ItemPanel, 0, "&Type:", this.TypeBox);
			this.TypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TypeBox.Items.AddRange(new object[] {
			"General Info",
			"Credit/Bank Card",
			"Personal Card",
			"Login Info",
			"Account Info"});
			this.TypeBox.Name = "TypeBox";
			this.TypeBox.SelectedIndexChanged += new System.EventHandler(this.TypeBox_SelectedIndexChanged);
			this.InfoLabels = new Label[DataStore.NumFields];
			this.InfoBoxes = new TextBox[DataStore.NumFields];
			for (int i = 0; i < DataStore.NumFields; i++)
			{
				this.InfoBoxes[i] = new TextBox();
				this.InfoLabels[i] = AddRow(this.ItemPanel, i + 1, String.Empty, this.InfoBoxes[i]);
				this.InfoBoxes[i].MaxLength = DataItem.InfoCharLen;
				this.InfoBoxes[i].Name = "Info" + (i + 1).ToString();
				this.InfoBoxes[i].TextChanged += new System.EventHandler(this.View_Changed);
			}
			AddRow(this.ItemPanel, 8, "&Note:", this.NoteBox);
			this.NoteBox.MaxLength = DataItem.NoteCharLen;
			this.NoteBox.Multiline = true;
			this.NoteBox.Name = "NoteBox";
			this.NoteBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.NoteBox.Height = 140;
			this.NoteBox.TextChanged += new System.EventHandler(this.View_Changed);
			// 
			// StatusBar
			// 
			this.StatusBar.Name = "StatusBar";
			// 
			// LockTimer
			// 
			this.LockTimer.Tick += new System.EventHandler(this.LockTimer_Tick);
			// 
			// MForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(660, 480);
			this.Controls.Add(this.ViewPanel);
			this.Controls.Add(this.Tree);
			this.Controls.Add(this.StatusBar);
			this.Controls.Add(this.MainMenu);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MainMenuStrip = this.MainMenu;
			this.Name = "MForm";
			this.Text = "PIFile";
			this.Shown += new System.EventHandler(this.MForm_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.Tree)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private static ToolStripMenuItem NewMenuItem(string Name, string Text, Keys Shortcut, EventHandler Click)
		{
			ToolStripMenuItem Item = new ToolStripMenuItem(Text, null, Click);
			Item.Name = Name;
			Item.ShortcutKeys = Shortcut;
			return Item;
		}

		/// <summary>
		/// Puts a label and its box on row iRow of Parent, and returns the label.
		/// </summary>
		private static Label AddRow(Control Parent, int iRow, string Text, Control Box)
		{
			Label RowLabel = new Label();
			RowLabel.AutoSize = true;
			// Rows are 27 pixels apart and the label sits 3 pixels lower than its box; row 2 puts
			// the label at y 67 and the box at y 64.
			RowLabel.Location = new System.Drawing.Point(10, 13 + iRow * 27);
			RowLabel.Text = Text;
			Box.Location = new System.Drawing.Point(120, 10 + iRow * 27);
			Box.Width = 280;
			Parent.Controls.Add(RowLabel);
			Parent.Controls.Add(Box);
			return RowLabel;
		}

		#region Data file
		/// <summary>
		/// Loads Conf.DataFilename when it exists, or offers to create it.
		/// </summary>
		private void OpenFile()
		{
			if (!File.Exists(Conf.DataFilename))
			{
				if (ShowMsg(String.Format(Res.GetString("CreateFile"), Conf.DataFilename), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					CreateFile();
				// A missing file is never loaded here; the new file is only started when the user
				// agrees.
				return;
			}

			Store = new DataStore(Conf);
			// The handlers are attached before Load, which raises them while it reads.
			Store.CheckPassword += new DataStore.CheckPasswordEventHandler(this.Store_CheckPassword);
			Store.LoadCategory += new DataStore.LoadCategoryEventHandler(this.Store_LoadCategory);
			Store.LoadItem += new DataStore.LoadItemEventHandler(this.Store_LoadItem);
			DataStore.LoadResult Result = Store.Load();
			if (Result != DataStore.LoadResult.Success)
			{
				// Failed has shown its own message already.
				if (Result != DataStore.LoadResult.Failed)
					ShowMsg(Res.GetString(Result.ToString()), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				Store.Dispose();
				Store = null;
				// On failure the tree is emptied of any nodes the events added before the failure.
				Tree.Nodes.Clear();
			}
			UpdateState();
		}

		/// <summary>
		/// Asks for a new password twice, then starts an empty data file at Conf.DataFilename.
		/// </summary>
		private void CreateFile()
		{
			string Pwd;
			string Pwd2;
			// Repeats until two entries match; a cancel at either prompt leaves no file open.
			while (true)
			{
				Pwd = AskPassword("New password:");
				if (Pwd == null)
					return;
				Pwd2 = AskPassword("Type the new password again:");
				if (Pwd2 == null)
					return;
				if (Pwd == Pwd2)
					break;
				ShowMsg(Res.GetString("PasswordMismatch"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}

			Store = new DataStore(Conf);
			Store.InitNewFile();
			Store.InitializeEncryption(Pwd);
			UpdateState();
		}

		/// <summary>
		/// Saves and closes the open data file, if any.
		/// </summary>
		private void CloseFile()
		{
			if (Store != null)
			{
				// Closing always saves first, with the tree as the source of the saved data.
				Store.Save(Tree.Nodes);
				Store.Dispose();
				Store = null;
			}
			Tree.Nodes.Clear();
			ShowView(null);
			UpdateState();
		}

		private string AskPassword(string Prompt)
		{
			using (PasswordForm PF = new PasswordForm(Prompt, Conf.HidePassword))
			{
				if (PF.ShowDialog(this) != DialogResult.OK)
					return null;
				return PF.Password;
			}
		}

		/// <summary>
		/// Asks until the password matches Hash, and returns it; null when the user cancels.
		/// PasswordCheck gets a copy, because its Dispose zeroes the array.
		/// </summary>
		private string AskFilePassword(byte[] Hash)
		{
			string Pwd;
			// A cancelled prompt returns null and ends the loop.
			while ((Pwd = AskPassword("Password for " + Path.GetFileName(Conf.DataFilename) + ":")) != null)
			{
				using (PasswordCheck Check = new PasswordCheck((byte[])Hash.Clone()))
				{
					if (Check.CheckPassword(Pwd))
						return Pwd;
				}
				ShowMsg(Res.GetString("WrongPassword"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			return null;
		}

		private DialogResult ShowMsg(string Text, MessageBoxButtons Buttons, MessageBoxIcon Icon)
		{
			return MessageBox.Show(this, Text, Application.SafeTopLevelCaptionFormat, Buttons, Icon);
		}

		private void Store_CheckPassword(object sender, CheckPasswordEventArgs e)
		{
			// e.Password is used as the hash to check against, and a null result marks the check
			// as failed.
			e.Pwd = AskFilePassword(e.Password);
			e.CheckPassed = (e.Pwd != null);
		}

		private void Store_LoadCategory(object sender, CategoryEventArgs e)
		{
			LastCat = AddNode(Tree.Nodes, e.Name, e.IconIndex, null);
		}

		private void Store_LoadItem(object sender, ItemEventArgs e)
		{
			// The node text is the decrypted description, read with DescLen as its byte length.
			AddNode(LastCat.Nodes, Store.DecryptString(e.AItem.Description, DataItem.DescLen), e.AItem.InfoIcon, e.AItem);
		}

		private static UltraTreeNode AddNode(TreeNodesCollection Nodes, string Text, int iIcon, DataItem Item)
		{
			UltraTreeNode Node = Nodes.Add(String.Empty, Text);
			Node.Override.NodeAppearance.Image = iIcon;
			// Items carry their DataItem in Tag and categories null; ShowView and StoreView tell
			// them apart by this.
			Node.Tag = Item;
			return Node;
		}

		/// <summary>
		/// Enables what needs an open file, and sets the timed lock to the options.
		/// </summary>
		private void UpdateState()
		{
			SaveItem.Enabled = ImportItem.Enabled = ExportItem.Enabled = EditMenu.Enabled = FieldNamesItem.Enabled = (Store != null);
			LockTimer.Interval = Conf.LockTime;
			// The timer only runs while a file is open and the timed lock option is on.
			LockTimer.Enabled = Conf.TimedLock && (Store != null);
		}
		#endregion

		#region Item view
		private void ShowView(UltraTreeNode Node)
		{
			bShowing = true;
			CurNode = Node;
			ViewPanel.Visible = (Node != null);
			StatusBar.Text = String.Empty;
			if (Node != null)
			{
				DataItem DI = (DataItem)Node.Tag;
				ItemPanel.Visible = (DI != null);
				// The image index is stored as an object on the node, so it is converted back to a
				// number.
				IconBox.Value = Convert.ToInt32(Node.Override.NodeAppearance.Image);
				DescBox.Text = (DI == null) ? Node.Text : Store.DecryptString(DI.Description, DataItem.DescLen);
				if (DI != null)
				{
					// Setting SelectedIndex raises TypeBox_SelectedIndexChanged, which relabels
					// the fields, but its write-back does nothing while bShowing is set.
					TypeBox.SelectedIndex = DI.Type;
					SetLabels(DI.Type);
					byte[][] Infos = new byte[][] { DI.Info1, DI.Info2, DI.Info3, DI.Info4, DI.Info5, DI.Info6, DI.Info7 };
					for (int i = 0; i < Infos.Length; i++)
						InfoBoxes[i].Text = Store.DecryptString(Infos[i], DataItem.InfoLen);
					NoteBox.Text = Store.DecryptString(DI.InfoNote, DataItem.NoteLen);
					StatusBar.Text = DI.ModifyDate.ToString();
				}
			}
			bShowing = false;
		}

		/// <summary>
		/// Writes the view back into the shown node and, for an item, its DataItem.
		/// </summary>
		private void StoreView()
		{
			// Cut trims to character lengths; a 130-character description keeps its first 128 in
			// both the node text and the encrypted field.
			CurNode.Text = Cut(DescBox.Text, DataItem.DescCharLen);
			CurNode.Override.NodeAppearance.Image = Convert.ToInt32(IconBox.Value);
			DataItem DI = (DataItem)CurNode.Tag;
			// A category stores only its name and icon in the node.
			if (DI == null)
				return;
			DI.Description = Encrypt(DescBox.Text, DataItem.DescCharLen, DataItem.DescLen);
			DI.Type = (short)TypeBox.SelectedIndex;
			DI.InfoIcon = Convert.ToInt16(IconBox.Value);
			DI.Info1 = Encrypt(InfoBoxes[0].Text, DataItem.InfoCharLen, DataItem.InfoLen);
			DI.Info2 = Encrypt(InfoBoxes[1].Text, DataItem.InfoCharLen, DataItem.InfoLen);
			DI.Info3 = Encrypt(InfoBoxes[2].Text, DataItem.InfoCharLen, DataItem.InfoLen);
			DI.Info4 = Encrypt(InfoBoxes[3].Text, DataItem.InfoCharLen, DataItem.InfoLen);
			DI.Info5 = Encrypt(InfoBoxes[4].Text, DataItem.InfoCharLen, DataItem.InfoLen);
			DI.Info6 = Encrypt(InfoBoxes[5].Text, DataItem.InfoCharLen, DataItem.InfoLen);
			DI.Info7 = Encrypt(InfoBoxes[6].Text, DataItem.InfoCharLen, DataItem.InfoLen);
			DI.InfoNote = Encrypt(NoteBox.Text, DataItem.NoteCharLen, DataItem.NoteLen);
			// Every stored change stamps the item with the current time.
			DI.ModifyDate = DateTime.Now;
			StatusBar.Text = DI.ModifyDate.ToString();
		}

		private static string Cut(string Text, int iCharLen)
		{
			return (Text.Length > iCharLen) ? Text.Substring(0, iCharLen) : Text;
		}

		private byte[] Encrypt(string Text, int iCharLen, int iLen)
		{
			return Store.EncryptString(Cut(Text, iCharLen), iLen);
		}

		/// <summary>
		/// Labels the fields of type iType: the file's own names for it, else the defaults.
		/// </summary>
		private void SetLabels(int iType)
		{
			// Field names are looked up by the type number as text, for example "1"; with no
			// entry, type 1 falls back to resource keys "Credit1" to "Credit7".
			List<string> Names = (List<string>)Store.GetFieldDescriptions()[iType.ToString()];
			for (int i = 0; i < InfoLabels.Length; i++)
				InfoLabels[i].Text = (Names != null) ? Names[i] : Res.GetString(LabelKeys[iType] + (i + 1).ToString());
		}

		private void View_Changed(object sender, System.EventArgs e)
		{
			if (!bShowing)
				StoreView();
		}

		private void TypeBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Labels change even while the view is being filled; the write-back below is skipped
			// then.
			SetLabels(TypeBox.SelectedIndex);
			View_Changed(sender, e);
		}

		private void Tree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ShowView((UltraTreeNode)e.Node);
		}
		#endregion

		#region Timed lock
		/// <summary>
		/// Keyboard (WM_KEYFIRST to WM_KEYLAST) and mouse (WM_MOUSEFIRST to WM_MOUSELAST) input
		/// restarts the lock timer.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			if (LockTimer.Enabled && ((m.Msg >= 0x100 && m.Msg <= 0x109) || (m.Msg >= 0x200 && m.Msg <= 0x20E)))
			{
				LockTimer.Stop();
				LockTimer.Start();
			}
			// Returning false lets every message go on to its control.
			return false;
		}

		/// <summary>
		/// Hides the data until the file's password is given again; Cancel closes the program.
		/// </summary>
		private void LockTimer_Tick(object sender, System.EventArgs e)
		{
			// Stopped first so no further tick fires while the modal password prompt runs.
			LockTimer.Stop();
			Tree.Visible = ViewPanel.Visible = MainMenu.Enabled = false;
			if (AskFilePassword(Store.GetPasswordHash()) == null)
			{
				Close();
				return;
			}
			Tree.Visible = MainMenu.Enabled = true;
			// ShowView makes ViewPanel visible again only when a node was shown before the lock.
			ShowView(CurNode);
			LockTimer.Start();
		}
		#endregion

		#region Events
		private void MForm_Shown(object sender, System.EventArgs e)
		{
			OpenFile();
		}

		private void MForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			CloseFile();
			Application.RemoveMessageFilter(this);
			// A minimized or maximized window saves RestoreBounds, so the next start opens at the
			// normal size.
			Conf.WinBound = (WindowState == FormWindowState.Normal) ? Bounds : RestoreBounds;
			Conf.Save();
		}

		/// <summary>
		/// Lets the user choose a data file with Dlg; a chosen one closes the open file and becomes
		/// Conf.DataFilename.
		/// </summary>
		private bool ChooseDataFile(FileDialog Dlg)
		{
			Dlg.Filter = "PIFile data (*.pnd)|*.pnd";
			if (Dlg.ShowDialog(this) != DialogResult.OK)
				return false;
			// The open file is saved and closed before the name changes, so it is written to its
			// own path.
			CloseFile();
			Conf.DataFilename = Dlg.FileName;
			return true;
		}

		private void NewFileItem_Click(object sender, System.EventArgs e)
		{
			if (ChooseDataFile(new SaveFileDialog()))
				CreateFile();
		}

		private void OpenItem_Click(object sender, System.EventArgs e)
		{
			if (ChooseDataFile(new OpenFileDialog()))
				OpenFile();
		}

		private void SaveItem_Click(object sender, System.EventArgs e)
		{
			Store.Save(Tree.Nodes);
		}

		private void ImportItem_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog Dlg = new OpenFileDialog();
			Dlg.Filter = "XML files (*.xml)|*.xml";
			if (Dlg.ShowDialog(this) == DialogResult.OK)
				new TextImport(Images.Images.Count - 1).ImportData(Dlg.FileName, Store, Tree.Nodes);
		}

		private void ExportItem_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog Dlg = new SaveFileDialog();
			Dlg.Filter = "XML files (*.xml)|*.xml";
			if (Dlg.ShowDialog(this) == DialogResult.OK)
				new TextExport().ToXml(Conf, Dlg.FileName, Tree.Nodes, Store);
		}

		private void ExitItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void NewCatItem_Click(object sender, System.EventArgs e)
		{
			// Selecting the new node raises Tree_AfterSelect, which shows it for renaming.
			Tree.SelectedNode = AddNode(Tree.Nodes, "New Category", 0, null);
		}

		/// <summary>
		/// Adds an item to the selected category, with every field set so that DataItem.Store can
		/// write it.
		/// </summary>
		private void NewInfoItem_Click(object sender, System.EventArgs e)
		{
			TreeNode Cat = Tree.SelectedNode;
			if (Cat == null)
				return;
			// With an item selected, the new item goes into that item's category.
			if (Cat.Parent != null)
				Cat = Cat.Parent;

			CurNode = AddNode(((UltraTreeNode)Cat).Nodes, String.Empty, 0, new DataItem());
			// The view is filled with bShowing set, then StoreView runs once so that every field
			// of the new DataItem is encrypted and set before it can be stored.
			bShowing = true;
			DescBox.Text = "New Item";
			IconBox.Value = 0;
			TypeBox.SelectedIndex = 0;
			foreach (TextBox Box in InfoBoxes)
				Box.Text = String.Empty;
			NoteBox.Text = String.Empty;
			bShowing = false;
			StoreView();
			Cat.Expand();
			Tree.SelectedNode = CurNode;
		}

		private void DeleteItem_Click(object sender, System.EventArgs e)
		{
			if (Tree.SelectedNode != null)
				Tree.SelectedNode.Remove();
			// The view follows whatever node the tree selects after the removal; no selection
			// hides it.
			ShowView((UltraTreeNode)Tree.SelectedNode);
		}

		private void FindItem_Click(object sender, System.EventArgs e)
		{
			using (FindForm FF = new FindForm(Images, Tree.Nodes, Store))
				FF.ShowDialog(this);
		}

		private void OptionsItem_Click(object sender, System.EventArgs e)
		{
			using (OptionForm OF = new OptionForm(Conf))
				OF.ShowDialog(this);
			// Reapplies the lock interval and the timer switch after the options may have changed.
			UpdateState();
		}

		private void FieldNamesItem_Click(object sender, System.EventArgs e)
		{
			using (FieldNameForm FNF = new FieldNameForm())
			{
				FNF.FieldDescs = Store.GetFieldDescriptions();
				FNF.ShowDialog(this);
			}
			// Relabels in case the names changed; SelectedIndex is -1 before any item has been
			// shown, and then nothing is relabelled.
			if (TypeBox.SelectedIndex >= 0)
				SetLabels(TypeBox.SelectedIndex);
		}
		#endregion
	}
}
