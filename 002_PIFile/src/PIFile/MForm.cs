#region Using directives

using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinStatusBar;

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

		public string Pwd;

		/// <summary>
		/// DefAction is not stored, and Pwd is left unset here.
		/// </summary>
		public CheckPasswordEventArgs([MarshalAs(UnmanagedType.U1)] bool DefAction, byte[] Pwd, int iVer) : base()
		{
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

	internal class CategoryEventArgs : EventArgs
	{
		public int IconIndex;

		public string Name;

		public CategoryEventArgs() : base()
		{

		}
	}

	internal class ItemEventArgs : EventArgs
	{

		public DataItem AItem;

		public ItemEventArgs() : base()
		{

		}
	}
}
