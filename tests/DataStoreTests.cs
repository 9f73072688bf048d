/*
 * Round-trip tests of DataStore through the Ui helpers. A saved tree must load back with its
 * category icon, encrypted fields and custom field names, and a wrong password must be refused
 * without touching the file. Version headers at or below a boundary must be turned away, and
 * encrypted text must be cut to its field size under a key that depends on the password.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Infragistics.Win.UltraWinTree;
using Xunit;

namespace PIFile.Tests
{
	public class DataStoreTests
	{
		[Fact]
		public void SavedFileLoadsBackWithItsPassword()
		{
			string File = Ui.TempFile(".pnd");
			UltraTree Tree = new UltraTree();
			DataStore Store = Ui.NewStore(File, "pass word");
			UltraTreeNode Cat = Tree.Nodes.Add("", "Cards");
			Cat.Override.NodeAppearance.Image = 3;
			Ui.AddItem(Store, Cat, "Visa", "4111 1111", "PIN in the safe");
			// Only type 1 gets custom names, and the test later expects type 0 to load back as
			// null.
			Store.GetFieldDescriptions()["1"] = new List<string>(new string[] { "A", "B", "C", "D", "E", "F", "G" });
			Store.Save(Tree.Nodes);
			Store.Dispose();

			UltraTree Loaded = new UltraTree();
			Assert.Equal(DataStore.LoadResult.Success, Ui.Load(File, "pass word", Loaded.Nodes, out Store));
			NodeEnumerator Cats = Loaded.Nodes.GetEnumerator();
			Assert.True(Cats.MoveNext());
			Assert.Equal("Cards", Cats.Current.Text);
			Assert.Equal(3, Convert.ToInt32(Cats.Current.Override.NodeAppearance.Image));
			Assert.Equal(1, Cats.Current.Nodes.Count);
			NodeEnumerator Items = Cats.Current.Nodes.GetEnumerator();
			Items.MoveNext();
			DataItem DI = (DataItem)Items.Current.Tag;
			Assert.Equal("Visa", Store.DecryptString(DI.Description, DataItem.DescLen));
			Assert.Equal("4111 1111", Store.DecryptString(DI.Info1, DataItem.InfoLen));
			// Fields that AddItem filled from empty strings must decrypt to an empty string.
			Assert.Equal("", Store.DecryptString(DI.Info7, DataItem.InfoLen));
			Assert.Equal("PIN in the safe", Store.DecryptString(DI.InfoNote, DataItem.NoteLen));
			Assert.Equal(1, DI.Type);
			Assert.Equal(2, DI.InfoIcon);
			Assert.Equal(new string[] { "A", "B", "C", "D", "E", "F", "G" }, (List<string>)Store.GetFieldDescriptions()["1"]);
			Assert.Null(Store.GetFieldDescriptions()["0"]);
			Assert.False(Cats.MoveNext());
			Store.Dispose();
		}

		[Fact]
		public void WrongPasswordIsRefusedAndTheFileIsKept()
		{
			string File = Ui.TempFile(".pnd");
			DataStore Store = Ui.NewStore(File, "right");
			Store.Save(new UltraTree().Nodes);
			byte[] Before = System.IO.File.ReadAllBytes(File);

			Assert.Equal(DataStore.LoadResult.AuthenticationFailed, Ui.Load(File, "wrong", new UltraTree().Nodes, out Store));
			// Saving the store whose password was refused must leave the file byte for byte as it
			// was before.
			Store.Save(new UltraTree().Nodes);
			Assert.Equal(Before, System.IO.File.ReadAllBytes(File));
		}

		[Fact]
		public void OlderVersionsAreNotRead()
		{
			string File = Ui.TempFile(".pnd");
			DataStore Store;
			// The file holds only the four bytes of an int. 350 must give ConversionRequired and
			// 349 VersionNotSupported, which fixes where the boundary between the two lies.
			System.IO.File.WriteAllBytes(File, BitConverter.GetBytes(350));
			Assert.Equal(DataStore.LoadResult.ConversionRequired, Ui.Load(File, "x", new UltraTree().Nodes, out Store));
			System.IO.File.WriteAllBytes(File, BitConverter.GetBytes(349));
			Assert.Equal(DataStore.LoadResult.VersionNotSupported, Ui.Load(File, "x", new UltraTree().Nodes, out Store));
		}

		[Fact]
		public void TextIsCutToTheFieldAndTheKeyFollowsThePassword()
		{
			DataStore Store = Ui.NewStore("unused", "one");
			// Seventy characters go into an Info field: the result is exactly InfoLen bytes and
			// decrypts to 64 characters, so longer text is cut, not refused.
			byte[] Data = Store.EncryptString(new string('x', 70), DataItem.InfoLen);
			Assert.Equal(DataItem.InfoLen, Data.Length);
			Assert.Equal(new string('x', 64), Store.DecryptString(Data, DataItem.InfoLen));

			DataStore Other = Ui.NewStore("unused", "two");
			Assert.NotEqual(Data, Other.EncryptString(new string('x', 70), DataItem.InfoLen));
		}
	}
}
