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
			Ui.AddItem(Store, Tree.Nodes.Add("", "Cat"), "Item", "", new string('.', 100) + "needle");
			FindForm Find = new FindForm(new ImageList(), Tree.Nodes, Store);
			Ui.Drive(delegate { Find.ShowDialog(); },
				F =>
				{
					Ui.Find<TextBox>(F, "FindBox").Text = "needle";
					Ui.Find<CheckBox>(F, "NoteFind").Checked = true;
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

	public class TextImportTests
	{
		[Fact]
		public void TypesPastTheLastFallBackToGeneral()
		{
			string File = Ui.TempFile(".xml");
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

		private static string Item(string Type)
		{
			return "<Item Icon=\"1\" Type=\"" + Type + "\"><Description>D</Description><Info1/><Info2/><Info3/>"
				+ "<Info4/><Info5/><Info6/><Info7/><Note/></Item>";
		}
	}

	public class ConfigsTests
	{
		[Fact]
		public void DefaultDataFileGoesInsideTheSyncFolder()
		{
			const string CeKey = "Software\\Microsoft\\Windows CE Services";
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
				Assert.Equal(Path.Combine(Personal + Path.DirectorySeparatorChar + "Sync Folder", "PIData4.pnd"), Conf.DataFilename);
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(CeKey, false);
			}
		}
	}
}
