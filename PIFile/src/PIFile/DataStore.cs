/*
 * Reads and writes a password-protected data file whose categories, items and per-type field-name
 * lists are handed out through events and accessors. Load reads a version number and a stored
 * password hash, then raises CheckPassword so a handler can approve the password. If approved, it
 * streams categories and items to the LoadCategory and LoadItem handlers and then reads the
 * field-name table. Save writes the same layout back from a tree of category nodes whose child
 * nodes carry DataItem tags, but only after a successful Load or InitNewFile. Category and field
 * names pass through the shared CryptObj, whose encryption must be initialized from a password
 * before use.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using ixleNor;

namespace PIFile
{
	internal class DataStore : IDisposable
	{
		// Event delegates
		public delegate void CheckPasswordEventHandler( object sender, CheckPasswordEventArgs e );
		public event CheckPasswordEventHandler CheckPassword;

		public delegate void PromptPasswordEventHandler( object sender, PromptPasswordEventArgs e );
		public event PromptPasswordEventHandler PromptPassword;

		public delegate void LoadCategoryEventHandler( object sender, CategoryEventArgs e );
		public event LoadCategoryEventHandler LoadCategory;

		public delegate void LoadItemEventHandler( object sender, ItemEventArgs e );
		public event LoadItemEventHandler LoadItem;

		// Enums
		public enum LoadResult
		{
			Success,
			Failed,
			VersionNotSupported,
			FileNotFound,
			AuthenticationFailed,
			ConversionRequired
		}

		// Members
		private CryptProvider CryptObj;
		private Configs Conf;
		private int iVersion;
		private ICryptoTransform DecryptAlg;
		private ICryptoTransform EncryptAlg;
		private UnicodeEncoding Enc;
		/// <summary>
		/// Set only by a completed Load or by InitNewFile; while false, Save writes nothing, so an
		/// unread or rejected file is never overwritten.
		/// </summary>
		private bool bLoadSuccess;
		/// <summary>
		/// Header hash, either read from the file or produced by InitializeEncryption. Save writes
		/// it back unchanged, so its length must equal HashLen for Load to read it again.
		/// </summary>
		private byte[] PwdHash;
		/// <summary>
		/// Keys are type indexes as strings "0" to "4"; each value is either null or a list of
		/// field names.
		/// </summary>
		private Hashtable FieldDescs;

		// Constants
		public static int LastDataVersion = 350;
		/// <summary>
		/// Version written by Save. Load accepts any version above LastDataVersion: a file stamped
		/// 400 proceeds, 350 returns ConversionRequired and 349 returns VersionNotSupported.
		/// </summary>
		public static int iDataVersion = 400;
		public static int PwdLen = 32;
		public static int HashLen = 20;
		public static int NumFields = 7;
		public static int FieldNameLen = 64;
		public static int NumTypes = 5;

		// Methods
		public DataStore( Configs ConfIn )
		{
			Conf = ConfIn;
			bLoadSuccess = false;
			Enc = new UnicodeEncoding();
			FieldDescs = new Hashtable();
			CryptObj = new CryptProvider();
			CryptObj.Initialize();
		}

		private void UninitProv()
		{
			CryptObj.Uninitialize();
		}

		public LoadResult Load()
		{
			BinaryReader DataReader = null;
			CheckPasswordEventArgs PwdArgs = null;
			short iLen;
			int i;
			ItemEventArgs IArgs;
			byte[] ArrStrBuffer;
			CategoryEventArgs CatArgs = null;
			List<string> FieldNames;
			byte[] Padded = null;

			IOException e;

			DataItem DI = null;
			IArgs = null;
			FieldNames = null;
			byte[] Padded2 = null;
			e = null;

			try
			{
				DataReader = new BinaryReader( new FileStream( Conf.DataFilename, FileMode.Open, FileAccess.Read ) );
				int iFileVersion = DataReader.ReadInt32();
				iVersion = iFileVersion;
				if ( iFileVersion < LastDataVersion )
				{
					return LoadResult.VersionNotSupported;
				}
				else if ( iFileVersion == LastDataVersion )
				{
					return LoadResult.ConversionRequired;
				}
				else
				{
					ArrStrBuffer = DataReader.ReadBytes( HashLen );
					PwdHash = ArrStrBuffer;
					PwdArgs = new CheckPasswordEventArgs( false, ArrStrBuffer, iVersion );
					// The handler decides CheckPassed and supplies Pwd; it is given the stored
					// hash to compare against.
					if ( this.CheckPassword != null ) this.CheckPassword( this, PwdArgs );

					if ( PwdArgs.CheckPassed )
					{
						// The hash is generated, the password text cleared and encryption
						// initialized before any record is read, and every DecrpytString call
						// below relies on that order.
						CryptObj.GeneratePasswordHash( PwdArgs.Pwd );
						PwdArgs.Pwd = String.Empty;
						CryptObj.InitializeEncryption();
						int iCats = DataReader.ReadInt32();
						for ( int iCat = 0; iCat < iCats; iCat++ )
						{
							CatArgs = new CategoryEventArgs();
							// Each category record is a short byte length, that many name bytes, a
							// short icon index, and an int item count followed by the items, which
							// DataItem reads itself using the file version.
							iLen = DataReader.ReadInt16();
							Padded = DataReader.ReadBytes( iLen );
							CatArgs.Name = CryptObj.DecrpytString( Padded, DataItem.DescLen );
							CatArgs.IconIndex = DataReader.ReadInt16();
							if ( this.LoadCategory != null ) this.LoadCategory( this, CatArgs );
							int iItems = DataReader.ReadInt32();
							for ( int iItem = 0; iItem < iItems; iItem++ )
							{
								DI = new DataItem( DataReader, iVersion );
								IArgs = new ItemEventArgs();
								IArgs.AItem = DI;
								if ( this.LoadItem != null ) this.LoadItem( this, IArgs );
							}
						}
						FieldDescs.Clear();
						for ( int iTypeIndex = 0; iTypeIndex < NumTypes; iTypeIndex++ )
						{							
							FieldNames = null;
							// A flag byte of 0 means NumFields length-prefixed names follow; any
							// other value stores null for that type index, matching what Save
							// writes.
							byte IsNull = DataReader.ReadByte();
							if ( IsNull == 0 )
							{
								FieldNames = new List<string>();
								for ( i = 0; i < NumFields; i++ )
								{
									iLen = DataReader.ReadInt16();	
									Padded2 = DataReader.ReadBytes( iLen );
									FieldNames.Add( CryptObj.DecrpytString( Padded2, FieldNameLen ) );
								}
							}
							FieldDescs.Add( iTypeIndex.ToString(), FieldNames );
						}
						bLoadSuccess = true;
					}
					else
					{
						return LoadResult.AuthenticationFailed;
					}
				}
			}
			catch ( IOException IOE )
			{
				e = IOE;
				MessageBox.Show( e.Message, Application.SafeTopLevelCaptionFormat, MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return LoadResult.Failed;
			}
			finally
			{
				if ( DataReader != null ) DataReader.Close();
			}

			return LoadResult.Success;
		}

		public bool Save( TreeNodesCollection Nodes )
		{
			short iLen;
			int c;
			string sRunDir = null;
			string sOldFile = null;
			BinaryWriter DataWriter = null;
			byte[] ArrStrBuffer = null;
			DataItem DI = null;
			List<string> FieldNames = null;
			byte[] Padded = null;
			IOException IOE = null;

			// Returns true without writing when nothing was loaded or initialized.
			if ( !bLoadSuccess ) return true;

			try
			{
				if ( File.Exists( Conf.DataFilename ) )
				{
					// A failed backup copy to name.bak beside the data file is reported but does
					// not stop the save.
					try
					{
						sOldFile = Path.Combine( Path.GetDirectoryName( Conf.DataFilename ), Path.GetFileNameWithoutExtension( Conf.DataFilename ) );
						sOldFile = sOldFile + ".bak";
						File.Copy( Conf.DataFilename, sOldFile, true );
					}
					catch ( IOException IOE2 )
					{
						IOE = IOE2;
						MessageBox.Show( IOE.Message, Application.SafeTopLevelCaptionFormat, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
					}
				}

				// The file is built in a temporary file and copied over the data file only once
				// fully written, so an exception while writing leaves the existing file as it was.
				sRunDir = Path.GetTempFileName();
				DataWriter = new BinaryWriter( new FileStream( sRunDir, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None ), Enc );

				try
				{
				DataWriter.Write( iDataVersion );
				byte[] ArrByte = PwdHash;
				DataWriter.Write( ArrByte, 0, ArrByte.Length );

				int iNum = Nodes.Count;
				DataWriter.Write( iNum );
				foreach ( UltraTreeNode CatNode in Nodes )
				{
					ArrStrBuffer = CryptObj.EncryptString( CatNode.Text, DataItem.DescLen );
					iLen = (short)ArrStrBuffer.Length;
					DataWriter.Write( iLen );
					DataWriter.Write( ArrStrBuffer );
					// The node's appearance image is stored as the icon index and must convert to
					// a short.
					short iPic = Convert.ToInt16( CatNode.Override.NodeAppearance.Image );
					DataWriter.Write( iPic );

					iNum = CatNode.Nodes.Count;
					DataWriter.Write( iNum );

					foreach ( UltraTreeNode DataNode in CatNode.Nodes )
					{
						// Every child node's Tag must hold a DataItem, which writes its own
						// record.
						DI = (DataItem)DataNode.Tag;
						DI.Store( DataWriter );
					}
				}

				// Field descriptions are written in key order "0", "1" and so on up to the table's
				// count, and Load expects NumTypes entries.
				for ( c = 0; c < FieldDescs.Count; c++ )
				{
					byte IsNull;
					FieldNames = (List<string>)FieldDescs[c.ToString()];
					if ( FieldNames == null )
					{
						IsNull = 1;
						DataWriter.Write( IsNull );
					}
					else
					{
						IsNull = 0;
						DataWriter.Write( IsNull );
						foreach ( string FieldName in FieldNames )
						{
							Padded = CryptObj.EncryptString( FieldName, FieldNameLen );
							iLen = (short)Padded.Length;
							DataWriter.Write( iLen );
							DataWriter.Write( Padded );
						}
					}
				}
				}
				finally
				{
					// Closing before the copy flushes the writer and releases the exclusive share,
					// so File.Copy can read the temporary file.
					DataWriter.Close();
				}

				File.Copy( sRunDir, Conf.DataFilename, true );
			}
			catch ( IOException IOE2 )
			{
				IOE = IOE2;
				MessageBox.Show( IOE.Message, Application.SafeTopLevelCaptionFormat, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
			}
			finally
			{
				// Runs on every path, including after a failed write.
				if ( sRunDir != null ) File.Delete( sRunDir );
			}

			return true;
		}

		/// <summary>
		/// Marks a fresh store as saveable, with a null field list for each type. Hashtable.Add
		/// throws on a key already present, so the table must be empty.
		/// </summary>
		public void InitNewFile()
		{
			bLoadSuccess = true;
			for ( int c = 0; c < NumTypes; c++ )
				FieldDescs.Add( c.ToString(), null );
		}

		public void InitializeEncryption( string Pwd )
		{
			// The new hash replaces PwdHash, so the next Save writes a header that matches this
			// password.
			CryptObj.GeneratePasswordHash( Pwd );
			PwdHash = CryptObj.GetPasswordHash();
			CryptObj.InitializeEncryption();
		}

		public Hashtable GetFieldDescriptions()
		{
			// Returns the live table, so changes callers make to it are what Save writes.
			return FieldDescs;
		}

		public byte[] GetPasswordHash()
		{
			return PwdHash;
		}

		public string DecryptString( byte[] StrData, int iMaxSize )
		{
			return CryptObj.DecrpytString( StrData, iMaxSize );
		}

		public byte[] EncryptString( string Str, int iMaxSize )
		{
			return CryptObj.EncryptString( Str, iMaxSize );
		}


		#region "IDisposable Support"
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				CryptObj.Uninitialize();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion
	}
}
