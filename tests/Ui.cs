using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PIFile.Tests
{
	/// <summary>
	/// Helpers: data files made through DataStore, and forms driven as a user would, one step
	/// for each form that comes up.
	/// </summary>
	internal static class Ui
	{
		public static string TempFile(string Ext)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Ext);
		}

		public static DataStore NewStore(string File, string Pwd)
		{
			Configs Conf = new Configs();
			Conf.DataFilename = File;
			DataStore Store = new DataStore(Conf);
			Store.InitNewFile();
			Store.InitializeEncryption(Pwd);
			return Store;
		}

		/// <summary>
		/// Adds an item with every field set under Cat, as the main window does.
		/// </summary>
		public static DataItem AddItem(DataStore Store, UltraTreeNode Cat, string Desc, string Info1, string Note)
		{
			DataItem DI = new DataItem();
			DI.Description = Store.EncryptString(Desc, DataItem.DescLen);
			DI.Info1 = Store.EncryptString(Info1, DataItem.InfoLen);
			DI.Info2 = DI.Info3 = DI.Info4 = DI.Info5 = DI.Info6 = DI.Info7 = Store.EncryptString("", DataItem.InfoLen);
			DI.InfoNote = Store.EncryptString(Note, DataItem.NoteLen);
			DI.Type = 1;
			DI.InfoIcon = 2;
			Cat.Nodes.Add("", Desc).Tag = DI;
			return DI;
		}

		/// <summary>
		/// Loads File with Pwd into Nodes; CheckPassword checks with PasswordCheck on a copy.
		/// </summary>
		public static DataStore.LoadResult Load(string File, string Pwd, TreeNodesCollection Nodes, out DataStore Store)
		{
			Configs Conf = new Configs();
			Conf.DataFilename = File;
			Store = new DataStore(Conf);
			UltraTreeNode Cat = null;
			Store.CheckPassword += delegate(object s, CheckPasswordEventArgs e)
			{
				using (PasswordCheck Check = new PasswordCheck((byte[])e.Password.Clone()))
					e.CheckPassed = Check.CheckPassword(Pwd);
				e.Pwd = Pwd;
			};
			Store.LoadCategory += delegate(object s, CategoryEventArgs e)
			{
				Cat = Nodes.Add("", e.Name);
				Cat.Override.NodeAppearance.Image = e.IconIndex;
			};
			Store.LoadItem += delegate(object s, ItemEventArgs e) { Cat.Nodes.Add("", "").Tag = e.AItem; };
			return Store.Load();
		}

		public static void SetRegistry(string Name, object Value)
		{
			Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\PIFile").SetValue(Name, Value);
		}

		public static T Find<T>(Control Parent, string Name) where T : Control
		{
			return (T)Parent.Controls.Find(Name, true)[0];
		}

		/// <summary>
		/// Clicks the button of the dialog Dlg that gives Result, once the current event is done;
		/// a message box, whose buttons set its result, gets the result itself.
		/// </summary>
		public static bool Click(Form Dlg, DialogResult Result)
		{
			if (!Dlg.Modal)
				return false;
			Button Found = FindButton(Dlg, Result);
			if (Found == null)
				Dlg.DialogResult = Result;
			else
				Dlg.BeginInvoke((MethodInvoker)Found.PerformClick);
			return true;
		}

		private static Button FindButton(Control Parent, DialogResult Result)
		{
			foreach (Control C in Parent.Controls)
			{
				Button Btn = C as Button;
				if (Btn != null && Btn.DialogResult == Result)
					return Btn;
				Btn = FindButton(C, Result);
				if (Btn != null)
					return Btn;
			}
			return null;
		}

		/// <summary>
		/// Types Pwd into the password dialog and confirms it.
		/// </summary>
		public static bool Password(Form Dlg, string Pwd)
		{
			if (!(Dlg is PasswordForm))
				return false;
			Find<TextBox>(Dlg, "PwdBox").Text = Pwd;
			return Click(Dlg, DialogResult.OK);
		}

		/// <summary>
		/// Runs Start, handing the topmost open form to each step in turn until the step takes it
		/// (returns true). A step that throws, or 30 seconds without progress, closes every form
		/// and fails the test.
		/// </summary>
		public static void Drive(Action Start, params Func<Form, bool>[] Steps)
		{
			Queue<Func<Form, bool>> Left = new Queue<Func<Form, bool>>(Steps);
			Exception Error = null;
			DateTime Deadline = DateTime.Now.AddSeconds(30);
			bool bDone = false;
			System.Threading.Thread Driver = new System.Threading.Thread(delegate()
			{
				while (!bDone)
				{
					System.Threading.Thread.Sleep(100);
					FormCollection Open = Application.OpenForms;
					if (Left.Count == 0 || Open.Count == 0)
						continue;
					Form Top = Open[Open.Count - 1];
					try
					{
						Top.Invoke((MethodInvoker)delegate
						{
							try
							{
								if (DateTime.Now > Deadline)
									throw new TimeoutException("Waiting for a step; top form: " + Top.Text);
								if (Top.Visible && Left.Count > 0 && Left.Peek()(Top))
								{
									Left.Dequeue();
									Deadline = DateTime.Now.AddSeconds(30);
								}
							}
							catch (Exception ex)
							{
								Error = ex;
								Left.Clear();
								for (int i = Open.Count - 1; i >= 0; i--)
									Open[i].Close();
							}
						});
					}
					catch (Exception)
					{
						// The form closed meanwhile.
					}
				}
			});
			Driver.IsBackground = true;
			Driver.Start();
			try
			{
				Start();
			}
			finally
			{
				bDone = true;
				Driver.Join();
			}
			if (Error != null)
				throw new Exception("A step failed", Error);
			Assert.Empty(Left);
		}
	}
}
