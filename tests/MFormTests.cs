/*
 * UI tests that point the registry at a temp data file, start the main window and answer each
 * dialog in order through Ui.Drive. One creates a file, adds a category and an item, and reopens
 * it to check the fields. The other checks that the timed lock hides the tree until the password
 * is typed again.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Xunit;

namespace PIFile.Tests
{
	public class MFormTests
	{
		/// <summary>
		/// BeginInvoke defers the click until the driver step has returned, because a click that
		/// opens a modal form would otherwise block inside the step.
		/// </summary>
		private static void Menu(Form F, string Name)
		{
			foreach (ToolStripMenuItem Top in Ui.Find<MenuStrip>(F, "MainMenu").Items)
				foreach (ToolStripItem Item in Top.DropDownItems)
					if (Item.Name == Name)
						F.BeginInvoke((MethodInvoker)Item.PerformClick);
		}

		[Fact]
		public void NewFileKeepsAnItemThatReopensDecrypted()
		{
			string File = Ui.TempFile(".pnd");
			Ui.SetRegistry("DataFile", File);
			Ui.SetRegistry("TimedLock", "0");
			int Step = 0;
			// For a missing data file: confirm creating it, then two different passwords whose
			// message is dismissed with OK, then a matching pair.
			Ui.Drive(MForm.Main,
				F => Ui.Click(F, DialogResult.Yes),
				F => Ui.Password(F, "first"),
				F => Ui.Password(F, "other"),
				F => Ui.Click(F, DialogResult.OK),
				F => Ui.Password(F, "secret"),
				F => Ui.Password(F, "secret"),
				F =>
				{
					if (!(F is MForm))
						return false;
					// The first two calls open menu commands and return false, so this same step
					// runs again once the new category and then the new item exist.
					switch (Step++)
					{
						case 0: Menu(F, "NewCatItem"); return false;
						case 1: Menu(F, "NewInfoItem"); return false;
					}
					Ui.Find<TextBox>(F, "DescBox").Text = "My Bank";
					Ui.Find<TextBox>(F, "Info2").Text = "12-34";
					Ui.Find<TextBox>(F, "NoteBox").Text = "Call first";
					F.Close();
					return true;
				});

			// The wrong password "secret!" must draw a message, answered with OK, before "secret"
			// opens the file.
			Ui.Drive(MForm.Main,
				F => Ui.Password(F, "secret!"),
				F => Ui.Click(F, DialogResult.OK),
				F => Ui.Password(F, "secret"),
				F =>
				{
					UltraTree Tree = Ui.Find<UltraTree>(F, "Tree");
					NodeEnumerator Cats = Tree.Nodes.GetEnumerator();
					Assert.True(Cats.MoveNext());
					Assert.Equal("New Category", Cats.Current.Text);
					NodeEnumerator Items = Cats.Current.Nodes.GetEnumerator();
					Assert.True(Items.MoveNext());
					Assert.Equal("My Bank", Items.Current.Text);
					Tree.SelectedNode = Items.Current;
					Assert.Equal("My Bank", Ui.Find<TextBox>(F, "DescBox").Text);
					Assert.Equal("12-34", Ui.Find<TextBox>(F, "Info2").Text);
					Assert.Equal("Call first", Ui.Find<TextBox>(F, "NoteBox").Text);
					F.Close();
					return true;
				});
		}

		[Fact]
		public void IdleWindowLocksUntilThePasswordAndCancelCloses()
		{
			string File = Ui.TempFile(".pnd");
			Ui.NewStore(File, "pw").Save(new UltraTree().Nodes);
			Ui.SetRegistry("DataFile", File);
			Ui.SetRegistry("TimedLock", "1");
			Ui.SetRegistry("LockTime", 300);
			Ui.Drive(MForm.Main,
				F => Ui.Password(F, "pw"),
				F =>
				{
					if (!(F is PasswordForm))
						return false;
					// OpenForms[0] is the main window, whose tree must stay hidden while the lock
					// prompt is up.
					Assert.False(Ui.Find<UltraTree>(Application.OpenForms[0], "Tree").Visible);
					return Ui.Password(F, "pw");
				},
				F => F is MForm && Ui.Find<UltraTree>(F, "Tree").Visible,
				F => Ui.Click(F, DialogResult.Cancel));
			Assert.Empty(Application.OpenForms);
		}
	}
}
