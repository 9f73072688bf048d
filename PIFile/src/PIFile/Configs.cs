/*
 * Holds the program's settings and stores them under the current user's Software\PIFile registry
 * key. Load reads each value with a default, and Save writes them back. WinBound's current fields
 * are Load's defaults, so they only matter if set before Load. GetSyncDir works out the default
 * data file folder from the device-sync keys. ResetLocation takes effect at the next Save, which
 * removes the stored data file path.
 */
#region Using directives

using System;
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
		/// <summary>
		/// When true, Save deletes DataFile instead of writing it, so the next Load rebuilds the
		/// default path.
		/// </summary>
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
			get
			{
				return this.mHidePassword;
			}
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
			get
			{
				return this.mTimedLock;
			}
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

		public static string GetSyncDir()
		{
			string result;
			RegistryKey key;
			RegistryKey PartnersKey;


			result = null;
			try
			{
				StringBuilder b = new StringBuilder("Software\\Microsoft\\Windows CE Services");
				key = Registry.CurrentUser.CreateSubKey(b.ToString());
				// Convert.ToString turns a missing value into an empty string, and that selects
				// the Partners fallback below.
				string DeviceName = Convert.ToString(key.GetValue("Last Device"));
				key.Close();
				if (DeviceName.Length == 0)
				{
					PartnersKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows CE Services\\Partners");
					// If there are no partner subkeys, the index throws and the catch returns
					// null.
					DeviceName = PartnersKey.GetSubKeyNames()[0];
					PartnersKey.Close();
				}
				b.AppendFormat("\\Partners\\{0}\\Services\\Synchronization", DeviceName);
				key = Registry.CurrentUser.CreateSubKey(b.ToString());
				result = Convert.ToString(key.GetValue("Briefcase Path"));
				key.Close();
				// The parts are joined by plain concatenation: a Personal folder of C:\Docs and a
				// briefcase path of \Briefcase give C:\Docs\Briefcase.
				result = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + result;
			}
			catch (Exception)
			{
			}
			return result;
		}

		public void Load()
		{
			RegistryKey Key;


			Key = Registry.CurrentUser.CreateSubKey("Software\\PIFile");
			// Booleans are saved as the strings "1" or "0" but default to the integer 1.
			// Convert.ToInt32 reads either form, so a missing value means true.
			mHidePassword = (Convert.ToInt32(Key.GetValue("HidePwd", 1)) == 1);
			this.mTimedLock = (Convert.ToInt32(Key.GetValue("TimedLock", 1)) == 1);
			this.mLockTime = Convert.ToInt32(Key.GetValue("LockTime", 60000));
			// A missing value converts from null to 0.
			this.mXmlEncoding = Convert.ToInt16(Key.GetValue("XmlEncode"));
			// The default file goes inside the sync folder; with no sync folder it is a bare
			// relative name.
			this.mDataFilename = Convert.ToString(Key.GetValue("DataFile", System.IO.Path.Combine(Configs.GetSyncDir() ?? String.Empty, "PIData4.pnd")));
			WinBound.X = Convert.ToInt32(Key.GetValue("WinX", WinBound.X));
			WinBound.Y = Convert.ToInt32(Key.GetValue("WinY", WinBound.Y));
			WinBound.Width = Convert.ToInt32(Key.GetValue("WinWidth", WinBound.Width));
			WinBound.Height = Convert.ToInt32(Key.GetValue("WinHeight", WinBound.Height));
			Key.Close();
		}

		public void Save()
		{
			RegistryKey Key;


			Key = Registry.CurrentUser.CreateSubKey("Software\\PIFile");
			Key.SetValue("XmlEncode", this.mXmlEncoding);
			Key.SetValue("HidePwd", mHidePassword ? "1" : "0");
			Key.SetValue("TimedLock", this.mTimedLock ? "1" : "0");
			Key.SetValue("LockTime", this.mLockTime);
			if (this.mResetLocation) {
				// Passing false makes deleting an absent value a no-op.
				Key.DeleteValue("DataFile", false);
			}
			else {
				Key.SetValue("DataFile", this.mDataFilename);
			}
			Key.SetValue("WinX", WinBound.X);
			Key.SetValue("WinY", WinBound.Y);
			Key.SetValue("WinWidth", WinBound.Width);
			Key.SetValue("WinHeight", WinBound.Height);
			Key.Close();
		}
	}
}
