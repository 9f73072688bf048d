/*
 * Tests of the smaller forms and helpers, each over a new DataStore and, where a dialog appears,
 * driven with Ui.Drive. They cover Find searching notes, the field-name dialog keeping and
 * resetting names per type, and XML import and export with type fallback and error reporting. They
 * also check that Configs saves options and picks the default data file path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Microsoft.Win32;
using Xunit;

namespace PIFile.Tests
{
	public class FindFormTests
	{
		[Fact]
		public void SearchInNoteFindsAWordPastTheFirst64Characters()
		{
			DataStore Store = Ui.NewStore("unused", "pw");
			UltraTree Tree = new UltraTree();
			// The word starts at character 101 of the note, well past the first 64.
			Ui.AddItem(Store, Tree.Nodes.Add("", "Cat"), "Item", "", new string('.', 100) + "needle");
			FindForm Find = new FindForm(new ImageList(), Tree.Nodes, Store);
			Ui.Drive(delegate { Find.ShowDialog(); },
				F =>
				{
					Ui.Find<TextBox>(F, "FindBox").Text = "needle";
					Ui.Find<CheckBox>(F, "NoteFind").Checked = true;
					// Deferring the click lets this step return first, so the next step sees the
					// results while the form is still open.
					F.BeginInvoke((MethodInvoker)Ui.Find<Button>(F, "FindBtn").PerformClick);
					return true;
				},
				F =>
				{
					Assert.Equal(1, Find.Results.Nodes.Count);
					return Ui.Click(F, DialogResult.Cancel);
				});
		}
	}

	public class FieldNameFormTests
	{
		[Fact]
		public void EditedNamesAreKeptAndDefaultsAreNull()
		{
			DataStore Store = Ui.NewStore("unused", "pw");
			FieldNameForm Names = new FieldNameForm();
			Names.FieldDescs = Store.GetFieldDescriptions();
			Names.FieldDescs["1"] = new System.Collections.Generic.List<string>(new string[] { "a", "b", "c", "d", "e", "f", "g" });
			Ui.Drive(delegate { Names.ShowDialog(); },
				F =>
				{
					Assert.Equal("Name", Ui.Find<TextBox>(F, "NameBox1").Text);
					Ui.Find<TextBox>(F, "NameBox1").Text = "Holder";
					// Switching to type 1 shows its custom "a", and the edit made to type 0 must
					// survive: after OK its first name is "Holder".
					Ui.Find<ListBox>(F, "TypeBox").SelectedIndex = 1;
					Assert.Equal("a", Ui.Find<TextBox>(F, "NameBox1").Text);
					// Default resets the shown type 1 to the standard names, which after OK are
					// stored as null instead of a list.
					F.BeginInvoke((MethodInvoker)Ui.Find<Button>(F, "DefaultBtn").PerformClick);
					return true;
				},
				F =>
				{
					Assert.Equal("Card Number", Ui.Find<TextBox>(F, "NameBox1").Text);
					return Ui.Click(F, DialogResult.OK);
				});
			Assert.Equal("Holder", ((System.Collections.Generic.List<string>)Names.FieldDescs["0"])[0]);
			Assert.Null(Names.FieldDescs["1"]);
		}
	}

	public class TextImportTests
	{
		[Fact]
		public void TypesPastTheLastFallBackToGeneral()
		{
			string File = Ui.TempFile(".xml");
			// With items of types 4 and 5, the asserts expect 4 to stay and 5 to become 0.
			System.IO.File.WriteAllText(File, "<PIFileItems Version=\"350\"><Category Name=\"C\" Icon=\"1\">"
				+ Item("4") + Item("5") + "</Category></PIFileItems>");
			DataStore Store = Ui.NewStore("unused", "pw");
			UltraTree Tree = new UltraTree();
			Assert.True(new TextImport(7).ImportData(File, Store, Tree.Nodes));

			NodeEnumerator Cats = Tree.Nodes.GetEnumerator();
			Cats.MoveNext();
			NodeEnumerator Items = Cats.Current.Nodes.GetEnumerator();
			Items.MoveNext();
			Assert.Equal(4, ((DataItem)Items.Current.Tag).Type);
			Items.MoveNext();
			Assert.Equal(0, ((DataItem)Items.Current.Tag).Type);
		}

		[Fact]
		public void ExportedXmlImportsBackDecrypted()
		{
			string File = Ui.TempFile(".xml");
			DataStore Store = Ui.NewStore("unused", "pw");
			UltraTree Tree = new UltraTree();
			// The & and < in the name and note must be escaped by the export and read back
			// unchanged.
			UltraTreeNode Cat = Tree.Nodes.Add("", "Logins & <Sites>");
			Cat.Override.NodeAppearance.Image = 5;
			Ui.AddItem(Store, Cat, "Mail", "me@example.org", "A note & more");
			Assert.True(new TextExport().ToXml(new Configs(), File, Tree.Nodes, Store));

			// The items are imported into a store with another password and decrypt under it, so
			// the fields are encrypted again on import.
			DataStore Other = Ui.NewStore("unused", "other");
			UltraTree Imported = new UltraTree();
			Assert.True(new TextImport(7).ImportData(File, Other, Imported.Nodes));
			NodeEnumerator Cats = Imported.Nodes.GetEnumerator();
			Cats.MoveNext();
			Assert.Equal("Logins & <Sites>", Cats.Current.Text);
			Assert.Equal(5, Convert.ToInt32(Cats.Current.Override.NodeAppearance.Image));
			NodeEnumerator Items = Cats.Current.Nodes.GetEnumerator();
			Items.MoveNext();
			DataItem DI = (DataItem)Items.Current.Tag;
			Assert.Equal("Mail", Items.Current.Text);
			Assert.Equal("me@example.org", Other.DecryptString(DI.Info1, DataItem.InfoLen));
			Assert.Equal("A note & more", Other.DecryptString(DI.InfoNote, DataItem.NoteLen));
			Assert.Equal(1, DI.Type);
		}

		[Fact]
		public void FilesThatCannotBeWrittenOrReadAreReportedAndReturnFalse()
		{
			string Bad = Ui.TempFile(".xml");
			DataStore Store = Ui.NewStore("unused", "pw");
			UltraTree Tree = new UltraTree();
			// Three failures run in one drive: export into a folder that does not exist (a fresh
			// temp name used as a directory), a Version of "3.5", and an item type of 40000. Each
			// failure's message is answered by one of the three OK steps, and every result must be
			// false.
			bool[] Results = new bool[3];
			Func<Form, bool> Ok = F => Ui.Click(F, DialogResult.OK);
			Ui.Drive(delegate
				{
					Results[0] = new TextExport().ToXml(new Configs(), Path.Combine(Ui.TempFile(""), "x.xml"), Tree.Nodes, Store);
					System.IO.File.WriteAllText(Bad, "<PIFileItems Version=\"3.5\"/>");
					Results[1] = new TextImport(7).ImportData(Bad, Store, Tree.Nodes);
					System.IO.File.WriteAllText(Bad, "<PIFileItems Version=\"350\"><Category Name=\"C\" Icon=\"1\">"
						+ Item("40000") + "</Category></PIFileItems>");
					Results[2] = new TextImport(7).ImportData(Bad, Store, Tree.Nodes);
				}, Ok, Ok, Ok);
			Assert.Equal(new bool[3], Results);
		}

		private static string Item(string Type)
		{
			return "<Item Icon=\"1\" Type=\"" + Type + "\"><Description>D</Description><Info1/><Info2/><Info3/>"
				+ "<Info4/><Info5/><Info6/><Info7/><Note/></Item>";
		}
	}

	public class ConfigsTests
	{
		[Fact]
		public void OptionsChosenInTheDialogAreSavedAndLoaded()
		{
			Configs Conf = new Configs();
			Conf.Load();
			OptionForm Options = new OptionForm(Conf);
			Ui.Drive(delegate { Options.ShowDialog(); },
				F =>
				{
					Ui.Find<CheckBox>(F, "HidePwd").Checked = false;
					Ui.Find<CheckBox>(F, "TimedLock").Checked = false;
					Ui.Find<ComboBox>(F, "LockTime").SelectedIndex = 3;
					Ui.Find<ComboBox>(F, "XmlEncode").SelectedIndex = 2;
					return Ui.Click(F, DialogResult.OK);
				});
			// The dialog only changes Conf, so Save must run before a fresh Configs can load the
			// chosen values.
			Conf.Save();

			Configs Loaded = new Configs();
			Loaded.Load();
			Assert.False(Loaded.HidePassword);
			Assert.False(Loaded.TimedLock);
			Assert.Equal(300000, Loaded.LockTime);
			Assert.Equal(2, Loaded.XmlEncoding);
		}


		[Fact]
		public void DefaultDataFileGoesInsideTheSyncFolder()
		{
			const string CeKey = "Software\\Microsoft\\Windows CE Services";
			// With no DataFile and no sync key, Load falls back to the bare name. Once a partner's
			// Briefcase Path is set, the file goes into that folder under Personal.
			Registry.CurrentUser.CreateSubKey("Software\\PIFile").DeleteValue("DataFile", false);
			Registry.CurrentUser.DeleteSubKeyTree(CeKey, false);
			try
			{
				Configs Conf = new Configs();
				Conf.Load();
				Assert.Equal("PIData4.pnd", Conf.DataFilename);

				Registry.CurrentUser.CreateSubKey(CeKey).SetValue("Last Device", "Dev");
				Registry.CurrentUser.CreateSubKey(CeKey + "\\Partners\\Dev\\Services\\Synchronization")
					.SetValue("Briefcase Path", Path.DirectorySeparatorChar + "Sync Folder");
				Conf.Load();
				string Personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				// The stored path begins with a separator, so the expected folder is Personal
				// joined to it by concatenation before PIData4.pnd is combined on.
				Assert.Equal(Path.Combine(Personal + Path.DirectorySeparatorChar + "Sync Folder", "PIData4.pnd"), Conf.DataFilename);
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(CeKey, false);
			}
		}
	}
}
