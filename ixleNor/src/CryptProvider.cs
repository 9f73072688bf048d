using System;
using System.Security.Cryptography;
using System.Text;

namespace ixleNor
{
	public partial class CryptProvider : IDisposable
	{
		static int BlockSize = 64;
		bool bInit;
		TripleDES Alg;
		byte[] PwdHash;
		byte[] KeyData;
		// Salts the key derivation, so the key differs from anything derived from the stored hash.
		static byte[] KeySalt = Encoding.ASCII.GetBytes("ixleNor.CryptProvider");
		

		//*** Constructor
		public CryptProvider() : base()
		{
			// by default it's not initialized
			bInit = false;
		}


		public void Initialize()
		{
			Alg = TripleDES.Create();
			Alg.BlockSize = BlockSize;
			Alg.Mode = CipherMode.CBC;
			Alg.Padding = PaddingMode.None;
		}

		public void Uninitialize()
		{
			if (PwdHash != null) Array.Clear(PwdHash, 0, PwdHash.Length);
			if (KeyData != null) Array.Clear(KeyData, 0, KeyData.Length);
			if (Alg != null) Alg.Clear();
			PwdHash = null;
			KeyData = null;
			Alg = null;
			bInit = false;
		}

		/// <summary>
		/// The hash is the SHA-1 of the password's UTF-16 bytes, as stored in the file header; the
		/// key material is derived from the password itself.
		/// </summary>
		public void GeneratePasswordHash(string Pwd)
		{
			byte[] PwdBytes = new UnicodeEncoding().GetBytes(Pwd);
			using (SHA1 Sha = SHA1.Create())
				PwdHash = Sha.ComputeHash(PwdBytes);
			using (Rfc2898DeriveBytes Derive = new Rfc2898DeriveBytes(PwdBytes, KeySalt, 1000))
				KeyData = Derive.GetBytes(24 + BlockSize / 8);
			Array.Clear(PwdBytes, 0, PwdBytes.Length);
		}

		/// <summary>
		/// Returns a copy, since Uninitialize zeroes the hash held here.
		/// </summary>
		public byte[] GetPasswordHash()
		{
			return (byte[])PwdHash.Clone();
		}

		public void InitializeEncryption()
		{
			byte[] Key = new byte[24];
			byte[] IV = new byte[BlockSize / 8];
			Array.Copy(KeyData, 0, Key, 0, Key.Length);
			Array.Copy(KeyData, Key.Length, IV, 0, IV.Length);
			Alg.Key = Key;
			Alg.IV = IV;
			Array.Clear(Key, 0, Key.Length);
			bInit = true;
		}

		/// <summary>
		/// Encrypts the UTF-16 bytes of Str, cut or zero-padded to iMaxSize bytes.
		/// </summary>
		public byte[] EncryptString(string Str, int iMaxSize)
		{
			byte[] Data = new byte[iMaxSize];
			byte[] StrBytes = new UnicodeEncoding().GetBytes(Str);
			Array.Copy(StrBytes, Data, Math.Min(StrBytes.Length, iMaxSize));
			Array.Clear(StrBytes, 0, StrBytes.Length);
			using (ICryptoTransform Enc = Alg.CreateEncryptor())
				return Enc.TransformFinalBlock(Data, 0, Data.Length);
		}

		/// <summary>
		/// Decrypts at most iMaxSize bytes of Data and returns the text before the padding.
		/// </summary>
		public string DecrpytString(byte[] Data, int iMaxSize)
		{
			byte[] Plain;
			using (ICryptoTransform Dec = Alg.CreateDecryptor())
				Plain = Dec.TransformFinalBlock(Data, 0, Math.Min(Data.Length, iMaxSize));
			string Str = new UnicodeEncoding().GetString(Plain);
			Array.Clear(Plain, 0, Plain.Length);
			int iEnd = Str.IndexOf('\0');
			return (iEnd < 0) ? Str : Str.Substring(0, iEnd);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Uninitialize();
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// disposable pattern - dispose with finalizer disable
			Dispose(true);
			// Called after Dispose(true) so the runtime skips finalizing this object.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
