#region Using directives

using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

#endregion

namespace PIFile
{
	internal class Configs
	{

		private short mXmlEncoding;
		private string mDataFilename;
		private bool mHidePassword = true;
		private bool mResetLocation;
		private bool mTimedLock = true;
		private int mLockTime = 60000;
		public System.Drawing.Rectangle WinBound;

		public Configs()
		{
		}

		public void ResetLocation() {
			this.mResetLocation = true;
		}

		public string DataFilename
		{
			get
			{
				return this.mDataFilename;
			}
			set
			{
				this.mDataFilename = value;
			}
		}

		public bool HidePassword
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.mHidePassword;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set
			{
				this.mHidePassword = value;
			}
		}

		public short XmlEncoding
		{
			get
			{
				return this.mXmlEncoding;
			}
			set
			{
				this.mXmlEncoding = value;
			}
		}

		public bool TimedLock
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.mTimedLock;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set
			{
				this.mTimedLock = value;
			}
		}

		public int LockTime
		{
			get
			{
				return this.mLockTime;
			}
			set
			{
				this.mLockTime = value;
			}
		}

		/// <summary>
		/// Builds the handheld synchronization folder path from the registry, or returns null when
		/// it cannot be resolved.
		/// </summary>
		public static string GetSyncDir()
		{
			string result;
			RegistryKey key;
			RegistryKey LreKey21;
			string[] LStrArray61;


			result = null;
			try
			{
				StringBuilder b = new StringBuilder("Software\\Microsoft\\Windows CE Services");
				key = Registry.CurrentUser.CreateSubKey(b.ToString());
				string LsName = Convert.ToString(key.GetValue("Last Device"));
				key.Close();
				if (LsName.Length == 0)
				{
					LreKey21 = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows CE Services\\Partners");
					LStrArray61 = LreKey21.GetSubKeyNames();
					// When "Last Device" is empty, the first partner subkey is taken; if there are
					// none this throws and the method returns null.
					LsName = LStrArray61[0];
					LreKey21.Close();
				}
				b.AppendFormat("\\Partners\\{0}\\Services\\Synchronization", LsName);
				key = Registry.CurrentUser.CreateSubKey(b.ToString());
				result = Convert.ToString(key.GetValue("Briefcase Path"));
				key.Close();
				// The briefcase path is appended to the Personal folder without a separator, so
				// the stored value is expected to begin with one.
				result = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + result;
			}
			catch (Exception)
			{
			}
			return result;
		}

		public void Load()
		{
			RegistryKey LreKey2;
			int iTmp;


			LreKey2 = Registry.CurrentUser.CreateSubKey("Software\\PIFile");
			// Only a stored value of exactly 1 counts as true, so a missing value defaults to true
			// but "0" or any other number gives false.
			iTmp = (Convert.ToInt32(LreKey2.GetValue("HidePwd", 1)) == 1) ? 1 : 0;
			mHidePassword = (iTmp != 0);
			iTmp = (Convert.ToInt32(LreKey2.GetValue("TimedLock", 1)) == 1) ? 1 : 0;
			this.mTimedLock = (iTmp != 0);
			this.mLockTime = Convert.ToInt32(LreKey2.GetValue("LockTime", 60000));
			// A missing XmlEncode value converts to 0.
			this.mXmlEncoding = Convert.ToInt16(LreKey2.GetValue("XmlEncode"));
			// The default file goes inside the sync folder; with no sync folder it is a bare
			// relative name.
			this.mDataFilename = Convert.ToString(LreKey2.GetValue("DataFile", System.IO.Path.Combine(Configs.GetSyncDir() ?? String.Empty, "PIData4.pnd")));
			// Window bounds keep their current values when the registry has none.
			WinBound.X = Convert.ToInt32(LreKey2.GetValue("WinX", WinBound.X));
			WinBound.Y = Convert.ToInt32(LreKey2.GetValue("WinY", WinBound.Y));
			WinBound.Width = Convert.ToInt32(LreKey2.GetValue("WinWidth", WinBound.Width));
			WinBound.Height = Convert.ToInt32(LreKey2.GetValue("WinHeight", WinBound.Height));
			LreKey2.Close();
		}

		public void Save()
		{
			RegistryKey LreKey2;
			string strTmp;
			string lsText;


			LreKey2 = Registry.CurrentUser.CreateSubKey("Software\\PIFile");
			// Booleans are saved as the strings "1" and "0", which Load converts back with
			// Convert.ToInt32.
			LreKey2.SetValue("XmlEncode", this.mXmlEncoding);
			if (mHidePassword) {
				lsText = "1";
			}
			else {
				lsText = "0";
			}
			LreKey2.SetValue("HidePwd", lsText);
			if (this.mTimedLock)
			{
				strTmp = "1";
			}
			else
			{
				strTmp = "0";
			}
			LreKey2.SetValue("TimedLock", strTmp);
			LreKey2.SetValue("LockTime", this.mLockTime);
			// After ResetLocation the stored DataFile is removed, so the next Load falls back to
			// the sync folder default.
			if (this.mResetLocation) {
				LreKey2.DeleteValue("DataFile", false);
			}
			else {
				LreKey2.SetValue("DataFile", this.mDataFilename);
			}
			LreKey2.SetValue("WinX", WinBound.X);
			LreKey2.SetValue("WinY", WinBound.Y);
			LreKey2.SetValue("WinWidth", WinBound.Width);
			LreKey2.SetValue("WinHeight", WinBound.Height);
			LreKey2.Close();
		}
	}
}
