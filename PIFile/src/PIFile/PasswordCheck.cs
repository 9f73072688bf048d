/*
 * Holds a stored password hash and checks candidate strings against it by hashing their UTF-16
 * bytes with SHA-1 or MD5, then comparing byte by byte. Dispose zeroes the stored array in place,
 * so it must follow the last check.
 */
using System;
using System.Data;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace PIFile
{
	class PasswordCheck : IDisposable
	{
		/// <summary>
		/// Refers to the caller's array, not a copy, so disposing also clears the caller's bytes.
		/// </summary>
		byte[] SrcPwd;

		[MethodImpl(MethodImplOptions.AggressiveInlining)] bool ComparePassswordHash(byte[] Pwd1, byte[] Pwd2)
		{
			// do compare
			if (Pwd1 == null)
			{
				if (Pwd2 == null) return true;
				//cmp failed
				return false;
			}

			if (Pwd2 == null)
			{
				//failed
				return false;
			}

			//check the full length
			int length1 = Pwd1.Length;
			if (length1 != Pwd2.Length) return false;

			// Each byte pair's XOR is ORed in, so diff stays zero only if all bytes match; 0x0A
			// against 0x0B gives 1. The loop never exits early.
			int diff = 0;
			for (int i = 0, maxlength = length1; i < maxlength; i++)  {
				diff |= (Pwd1[i] ^ Pwd2[i]);
			}

			bool same = (diff == 0);
			return same;
		}
		
		public PasswordCheck(byte[] SrcPassword)
		{
			SrcPwd = SrcPassword;
		}

		private void ErasePassword()
		{
			//erase impl
			byte[] ToClean = SrcPwd;
			// clean; a check built with no stored hash has nothing to erase
			if (ToClean != null)
				Array.Clear(ToClean, 0, ToClean.Length);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)] public bool CheckPassword(String Pwd)
		{
			byte[] DstHash;
			
			SHA1CryptoServiceProvider Sha=new SHA1CryptoServiceProvider();
			UnicodeEncoding unicode=new UnicodeEncoding();
			// UnicodeEncoding yields UTF-16 little-endian, so "ab" hashes 61 00 62 00; the stored
			// hash must match that encoding.
			DstHash = Sha.ComputeHash(unicode.GetBytes(Pwd));

			try
			{
				return ComparePassswordHash(SrcPwd, DstHash);
			}
			finally
			{
				//free memory
				Sha.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)] public bool CheckPasswordMD5(String Pwd)
		{
			byte[] DstHash;

			MD5CryptoServiceProvider Md5 = new MD5CryptoServiceProvider();
			UnicodeEncoding unicode = new UnicodeEncoding();
			DstHash = Md5.ComputeHash(unicode.GetBytes(Pwd));

			try
			{
				return ComparePassswordHash(SrcPwd, DstHash);
			}
			finally
			{
				//free memory
				Md5.Clear();
			}
		}
		#region IDisposable Members
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				//erase impl
				this.ErasePassword();
			}
		}
		
		public void Dispose()
		{
			// Call the derivate-aware part
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion

	}
}
